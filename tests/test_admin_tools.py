"""管理工具：成绩统计与导出、系统设置、备份与还原、登录日志、在线用户（issue 8）。"""
import datetime
import html
import io
import re
import sqlite3
import zipfile

from conftest import post_form

TODAY = datetime.date.today().strftime('%Y-%m-%d')
NOW = datetime.datetime.now().strftime('%Y-%m-%d %H:%M:%S')
MD5_123 = '202cb962ac59075b964b07152d234b70'  # 密码 123


def text(r):
    """页面去掉标签后的可见文字。"""
    return ' '.join(html.unescape(re.sub(r'<[^>]+>', ' ', r.text)).split())


def add_user(site, user_id, user_no, name, office=1, kind=1, power=2):
    con = site.db()
    con.execute("INSERT INTO TestUser(UserID,UserNO,UserName,UserPSW,UserPower,OfficeID,UserKindID,DutyID) "
                "VALUES(?,?,?,?,?,?,?,1)", (user_id, user_no, name, MD5_123, power, office, kind))
    con.commit()
    con.close()


def alert(r):
    m = re.search(r"alert\('([^']*)'", r.text)
    return m.group(1) if m else ''


# ---------- 成绩统计 ----------

def arrange_exam_results(site):
    add_user(site, 11, 'tj001', '张统计', office=1)
    add_user(site, 12, 'tj002', '李统计', office=2, kind=2)
    con = site.db()
    con.execute("INSERT INTO Office(OfficeID,Office,SortID) VALUES(2,'内科',1)")
    con.execute("INSERT INTO UserKind(UserKindID,UserKind,SortID) VALUES(2,'护士',1)")
    con.execute("INSERT INTO ExamLog(ExamLogID,ExamName,TestNum,Score,ExamStartTime,ExamEndTime,AddUserID) "
                "VALUES(1,'内科月考',10,100,?,?,1)", (TODAY + ' 08:00:00', TODAY + ' 23:00:00'))
    for rid, uid, score, end in ((1, 11, 80, '09:30:00'), (2, 11, 90, '10:30:00'), (3, 12, 70, '')):
        con.execute("INSERT INTO ExamReplyLog(ExamReplyLogID,ExamLogID,UserID,ReplyStartTime,ReplyEndTime,UserScore) "
                    "VALUES(?,1,?,?,?,?)", (rid, uid, TODAY + ' 09:00:00', TODAY + ' ' + end if end else '', score))
    # 一名考生尚未开考（ReplyStartTime 为空），不计入
    con.execute("INSERT INTO ExamReplyLog(ExamReplyLogID,ExamLogID,UserID,UserScore) VALUES(4,1,1,0)")
    # 随机命题考试：总分来自 RandExamRange（10 题 x 2 分）
    con.execute("INSERT INTO RandExamLog(RandExamLogID,ExamName,ExamStartTime,ExamEndTime,AddUserID) "
                "VALUES(1,'随机抽考',?,?,1)", (TODAY + ' 08:00:00', TODAY + ' 23:00:00'))
    con.execute("INSERT INTO RandExamRange(RandExamLogID,Styleid,TestNum,TKID,Score) VALUES(1,1,10,1,2)")
    con.execute("INSERT INTO RandExamReplyLog(RandExamLogID,UserID,ReplyStartTime,ReplyEndTime,UserScore) "
                "VALUES(1,12,?,?,15)", (TODAY + ' 11:00:00', TODAY + ' 11:20:00'))
    con.commit()
    con.close()


def stat_values(**kw):
    v = {'tbxStartTime': TODAY, 'tbxEndTime': TODAY, 'rdBtnlExam': '1'}
    v.update(kw)
    return v


def test_statistics_show_results_and_export(site):
    arrange_exam_results(site)
    s, _ = site.login()
    url = site.url('Admin_Statistics.aspx')
    r = post_form(s, url, stat_values(), 'btnSearch')
    t = text(r)
    assert '张统计' in t and '李统计' in t and '内科月考' in t
    # 每位考生一行平均成绩：张 (80+90)/2，李 70；未开考的管理员不出现
    assert re.findall(r'平均成绩：([\d.]+)', t) == ['85.0', '70.0']
    assert '未交卷' in t and '管理员' not in t.split('成绩 ', 1)[1]

    # 按科室筛选
    r = post_form(s, url, stat_values(ddlOffice='2'), 'btnSearch')
    assert '李统计' in text(r) and '张统计' not in text(r)

    # 随机命题考试：总分 = 10 x 2
    r = post_form(s, url, stat_values(rdBtnlExam='2'), 'btnSearch')
    t = text(r)
    assert '随机抽考' in t and ' 20 15 ' in t + ' '

    # Excel 导出：真正的 .xls（OLE2），含考生与成绩
    r = post_form(s, url, stat_values(tbxUserNo='tj002'), 'btnExcel')
    assert r.content[:4] == b'\xd0\xcf\x11\xe0'
    assert '李统计'.encode('utf-16-le') in r.content and '内科月考'.encode('utf-16-le') in r.content
    assert b'70' in r.content
    assert 'Statistics_user.xls' in r.headers.get('Content-Disposition', '')

    # TXT 导出
    r = post_form(s, url, stat_values(), 'btnexpr')
    body = r.content.decode('utf-8')
    assert body.startswith('编号\t考生') and '张统计' in body and '平均成绩：85.0' in body


def test_statistics_avg_by_office_and_kind(site):
    s, _ = site.login()
    url = site.url('Admin_Statistics_Avg.aspx')
    r = post_form(s, url, stat_values(), 'btnSearch')
    t = text(r)
    # 科室 x 用户类别：默认科室/管理员 = 张 (80, 90)，内科/护士 = 李 70
    assert re.search(r'默认科室 管理员 [\d: -]+至[\d: -]+ 85(\.0)?\b', t)
    assert re.search(r'内科 护士 [\d: -]+至[\d: -]+ 70(\.0)?\b', t)
    r = post_form(s, url, stat_values(), 'btnExcel')
    assert r.content[:4] == b'\xd0\xcf\x11\xe0' and '内科'.encode('utf-16-le') in r.content
    r = post_form(s, url, stat_values(), 'btnexpr')
    assert '护士' in r.content.decode('utf-8')
    # 未填日期：提示
    r = post_form(s, url, stat_values(tbxStartTime=''), 'btnSearch')
    assert alert(r) == '请设置日期'
