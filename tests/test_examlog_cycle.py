"""统一命题（ExamLog）的考试与阅卷：添加考生、考生参加考试并交卷、答题情况、手工阅卷、成绩与分析、拒收交卷。"""
import datetime
import hashlib
import html
import io
import os
import re
import zipfile

import pytest

from conftest import ROOT, post_form

# 试卷：两道 A1 型题（每题 3 分）与两道判断题（每题 2 分），满分 10 分
QUESTIONS = [  # (AllTestid, 表, 题ID, StyleID, 题干, 答案)
    (1, 'ATEST', 11, 1, '正常成人体温约为', 'A'),
    (2, 'ATEST', 12, 1, '人体最大的器官是', 'C'),
    (3, 'PDTEST', 21, 2, '心脏有四个腔', 'A'),
    (4, 'PDTEST', 22, 2, '红细胞有细胞核', 'B'),
]
STYLE_SCORE = {1: 3.0, 2: 2.0}


def now(delta_minutes=0):
    t = datetime.datetime.now() + datetime.timedelta(minutes=delta_minutes)
    return t.strftime('%Y-%m-%d %H:%M:%S')


def paper_ddl():
    """ExamLogdb.CreateExamLogTest 中建立试卷库的语句（代码自身的表结构）。"""
    src = open(os.path.join(ROOT, '006_AppCode/src/App_Code/ExamLogDb.cs'), encoding='utf-8').read()
    body = src[src.index('public static void CreateExamLogTest'):src.index('public static string GetConnectionString')]
    return re.findall(r'creatSql = "(.*?)";', body)


def make_exam(site, name='内科三基考试', start=-60, end=60, minutes=60):
    """按设置页面（issue5a）所写的那样，写一条 ExamLog 记录和它的试卷库 ExamMaindb/ExamLogTest_<id>.db。"""
    con = site.db()
    cur = con.execute(
        "INSERT INTO ExamLog (ExamName, TestNum, Score, ExamStartTime, ExamEndTime, ExamMinutes, IsExamEnd, AddUserID,"
        " AddTime, ReadMe, IsOpenScore, IsConfuse, IsViewDetailTest, IsExamLimitIP, ExamLimitIP, TKID)"
        " VALUES (?, 4, 10, ?, ?, ?, 'FALSE', 1, ?, '请认真作答', 'TRUE', 'FALSE', 'TRUE', 'FALSE', '', -1)",
        (name, now(start), now(end), minutes, now()))
    exam_id = cur.lastrowid
    con.commit()
    con.close()
    import sqlite3
    paper = sqlite3.connect(os.path.join(site.path, 'ExamMaindb', 'ExamLogTest_%d.db' % exam_id))
    for sql in paper_ddl():
        paper.executescript(sql)
    paper.execute("INSERT INTO Style VALUES (1, 'A1', 'A1型题：每道题有五个备选答案', 3, 'ATEST', 1, 'TRUE', 1, 1)")
    paper.execute("INSERT INTO Style VALUES (2, '判断题', '判断下列说法是否正确', 2, 'PDTEST', 2, 'TRUE', 1, 7)")
    for all_id, table, tid, style, title, answer in QUESTIONS:
        paper.execute("INSERT INTO AllTest (AllTestid, TableName, TableID, StyleID, CptID, TKID, OldAllTestid, OldTableID)"
                      " VALUES (?, ?, ?, ?, 1000, 1, ?, ?)", (all_id, table, tid, style, all_id, tid))
        if table == 'ATEST':
            paper.execute("INSERT INTO ATest VALUES (?, ?, '36.5℃', '38℃', '皮肤', '35℃', '40℃', '', ?, 5)",
                          (tid, title, answer))
        else:
            paper.execute("INSERT INTO PDTest VALUES (?, ?, '对', '错', ?)", (tid, title, answer))
    paper.commit()
    paper.close()
    return exam_id


def add_examinee(site, no, name):
    con = site.db()
    cur = con.execute("INSERT INTO TestUser (UserNO, UserName, UserPSW, UserPower) VALUES (?, ?, ?, 2)",
                      (no, name, hashlib.md5('123'.encode('utf-8')).hexdigest()))
    con.commit()
    uid = cur.lastrowid
    con.close()
    return uid


def enrol(site, admin, exam_id, uid):
    """经 Admin_ExamLog_UserAdd 勾选一名考生加入考试。"""
    url = site.url('Admin_ExamLog_UserAdd.aspx?ExamLogID=%d' % exam_id)
    return post_form(admin, url, {'cbbUserID_%d' % uid: str(uid)}, 'btnAddSelectUser')


def reply_row(site, exam_id, uid):
    con = site.db()
    row = con.execute("SELECT ExamReplyLogID, UserScore, IsReplyEnd FROM ExamReplyLog WHERE ExamLogID=? AND UserID=?",
                      (exam_id, uid)).fetchone()
    con.close()
    return row


def hand_in(site, s, exam_id, uid, replies):
    """打开 Exam_Test，按页面给出的表单字段作答（replies: AllTestid -> 选项），提交到表单的 action。"""
    page = s.get(site.url('Exam_Test.aspx?ExamLogID=%d' % exam_id), headers={'Referer': site.url('AllExam.aspx')})
    assert page.status_code == 200, page.text
    m = re.search(r"<form id='form1' name='form1' action='([^']*)'", page.text)
    assert m, page.text
    action = html.unescape(m.group(1))
    data = {}
    for name, value in re.findall(r"<input name='(Score_[^']*)' type='hidden' id='[^']*' value='([^']*)'", page.text):
        data[name] = value
    for all_id, choice in replies.items():
        names = set(re.findall(r"name='(Reply_%d_[^']*)'" % all_id, page.text))
        assert len(names) == 1, page.text
        data[names.pop()] = choice
    return page, s.post(site.url(action), data=data, headers={'Referer': site.url('Exam_Test.aspx')})


@pytest.fixture(scope='module')
def cycle(site):
    """一场进行中的考试、一名已经交卷的考生（两题对、两题错），供后续管理页面查看。"""
    exam_id = make_exam(site)
    uid = add_examinee(site, 'ks01', '考生甲')
    admin, _ = site.login()
    enrol(site, admin, exam_id, uid)
    s, _ = site.login('ks01', '123')
    page, result = hand_in(site, s, exam_id, uid, {1: 'A', 2: 'B', 3: 'A'})
    return dict(exam_id=exam_id, uid=uid, admin=admin, page=page, result=result)


def test_enrol_examinee(site):
    exam_id = make_exam(site, '报名考试')
    uid = add_examinee(site, 'ks02', '考生乙')
    admin, _ = site.login()
    r = enrol(site, admin, exam_id, uid)
    assert '成功添加指定的考生' in r.text
    assert reply_row(site, exam_id, uid)[2] == 'FALSE'
    r = admin.get(site.url('Admin_ExamLog_User.aspx?ExamLogID=%d' % exam_id))
    assert '报名考试' in r.text and '考生乙' in r.text and '考生交卷后才能察看其答题情况' in r.text
    # 已加入的考生不再出现在可选名单中
    r = admin.get(site.url('Admin_ExamLog_UserAdd.aspx?ExamLogID=%d' % exam_id))
    assert 'cbbUserID_%d' % uid not in r.text


def test_sit_and_hand_in(site, cycle):
    page, result = cycle['page'], cycle['result']
    assert '内科三基考试' in page.text and 'var Seconds=' in page.text
    assert '正常成人体温约为' in page.text and '心脏有四个腔' in page.text
    assert result.status_code == 200, result.text
    assert '恭喜' not in result.text and '遗憾，您的考试成绩如下' in result.text
    row = reply_row(site, cycle['exam_id'], cycle['uid'])
    assert row[1] == 5.0 and row[2] == 'TRUE'  # 3（第1题）+ 2（第3题）
    # 答题库写在 ExamLog/ 下，各题对错与得分按标准答案评定
    import sqlite3
    path = os.path.join(site.path, 'ExamLog', 'ExamLog_%d_%d.db' % (cycle['exam_id'], row[0]))
    con = sqlite3.connect(path)
    got = con.execute("SELECT AllTestid, Answer, Reply, Score, UserScore, IsRight FROM ExamReplyDetailLog ORDER BY AllTestid").fetchall()
    con.close()
    assert got == [(1, 'A', 'A', 3.0, 3.0, 'TRUE'), (2, 'C', 'B', 3.0, 0.0, 'FALSE'),
                   (3, 'A', 'A', 2.0, 2.0, 'TRUE'), (4, 'B', '?', 2.0, 0.0, 'FALSE')]


def test_all_exam_lists_open_exams_only(site):
    exam_id = make_exam(site, '外科考试')
    uid = add_examinee(site, 'ks03', '考生丙')
    admin, _ = site.login()
    enrol(site, admin, exam_id, uid)
    s, _ = site.login('ks03', '123')
    r = s.get(site.url('AllExam.aspx'))
    assert "Exam_Test.aspx?ExamLogID=%d" % exam_id in r.text and '外科考试' in r.text
    # 限定 IP 段之外的考生看到受限提示；考试结束后不再列出
    con = site.db()
    con.execute("UPDATE ExamLog SET IsExamLimitIP='TRUE', ExamLimitIP='10.0.0.1-10.0.0.9' WHERE ExamLogID=?", (exam_id,))
    con.commit()
    r = s.get(site.url('AllExam.aspx'))
    assert '此IP受限，不能参加考试' in r.text and 'Exam_Test.aspx?ExamLogID=%d' % exam_id not in r.text
    con.execute("UPDATE ExamLog SET IsExamEnd='TRUE' WHERE ExamLogID=?", (exam_id,))
    con.commit()
    con.close()
    r = s.get(site.url('AllExam.aspx'))
    assert '外科考试' not in r.text and '目前没有试卷' in r.text


def test_admin_sees_answers_and_grades_by_hand(site, cycle):
    admin, exam_id = cycle['admin'], cycle['exam_id']
    rid = reply_row(site, exam_id, cycle['uid'])[0]
    r = admin.get(site.url('Admin_ExamLog_User.aspx?ExamLogID=%d' % exam_id))
    assert 'Admin_ExamLog_UserGrade.aspx?ExamReplyLogID=%d' % rid in r.text
    r = admin.get(site.url('Admin_ExamLog_UserReply.aspx?ExamReplyLogID=%d&ExamLogID=%d' % (rid, exam_id)))
    assert '试卷总分：10，用户得分：5' in r.text
    assert '<font color=red>B</font>' in r.text and '人体最大的器官是' in r.text
    # 手工阅卷：第2题给 1 分，超过题型分值的分数被拒绝
    url = site.url('Admin_ExamLog_UserGrade.aspx?ExamReplyLogID=%d&ExamLogID=%d' % (rid, exam_id))
    page = admin.get(url)
    assert '考生甲' in page.text
    page = post_form(admin, url, {}, page=page, event_target='grvTest', event_argument='Edit$1')
    box = re.search(r'name="(grvTest\$[^"]*)" type="text" value="0"', page.text) or \
        re.search(r'type="text" value="0" name="(grvTest\$[^"]*)"', page.text)
    assert box, page.text
    upd = re.search(r"__doPostBack\('([^']*)','Update\$1'\)", page.text)
    target = upd.group(1) if upd else 'grvTest'
    r = post_form(admin, url, {box.group(1): '9'}, page=page, event_target=target, event_argument='Update$1')
    assert '分值太大' in r.text
    assert reply_row(site, exam_id, cycle['uid'])[1] == 5.0
    r = post_form(admin, url, {box.group(1): '1'}, page=page, event_target=target, event_argument='Update$1')
    assert '用户得分：6' in r.text
    assert reply_row(site, exam_id, cycle['uid'])[1] == 6.0
    # 考生的整张试卷（含考生答案）与 Word 导出
    url = site.url('Admin_ExamLog_ShowTest.aspx?ExamReplyLogID=%d&ExamLogID=%d' % (rid, exam_id))
    r = post_form(admin, url, {'rdBtnLines': '1'}, 'btnLine')
    assert '考生甲' in r.text and '用户答案：</B>B' in r.text and '得分：<U>&nbsp;6&nbsp;' in r.text
    w = post_form(admin, url, {}, 'btnExport2Word', page=r)
    assert 'ms-word' in w.headers.get('Content-Type', '')
    assert '人体最大的器官是' in w.content.decode('gb2312', 'replace')


def test_export_all_answer_sheets(site, cycle):
    admin, exam_id = cycle['admin'], cycle['exam_id']
    url = site.url('Admin_ExamLog_User.aspx?ExamLogID=%d' % exam_id)
    r = post_form(admin, url, {}, 'btnExportAll')
    z = zipfile.ZipFile(io.BytesIO(r.content))
    names = z.namelist()
    assert len(names) == 1 and names[0].endswith('_ks01_考生甲.doc'), names
    assert '用户答案：</B>B' in z.read(names[0]).decode('utf-8')


def test_score_list_and_analysis(site, cycle):
    admin, exam_id = cycle['admin'], cycle['exam_id']
    url = site.url('Admin_ExamLog_Score.aspx?ExamLogID=%d' % exam_id)
    r = post_form(admin, url, {'txbJGX': '6'}, 'btnAnalyse')
    assert '内科三基考试　(总分：10分)' in r.text
    row = re.search(r'<td[^>]*>ks01</td>.*?</tr>', r.text, re.S).group(0)
    assert '>6<' in row and '及格' in row and '不及格' not in row
    r = post_form(admin, url, {'txbJGX': '8'}, 'btnAnalyse')
    row = re.search(r'<td[^>]*>ks01</td>.*?</tr>', r.text, re.S).group(0)
    assert '不及格' in row
    w = post_form(admin, url, {'txbJGX': '8'}, 'btnExportToWord', page=r)
    assert 'ms-word' in w.headers.get('Content-Type', '') and '考生甲' in w.content.decode('gb2312', 'replace')
    url = site.url('Admin_ExamLog_Analyse.aspx?ExamLogID=%d' % exam_id)
    r = post_form(admin, url, {'txbJGX': '6'}, 'btnAnalyse')
    total = re.search(r'<td[^>]*>合计</td>(.*?)</tr>', r.text, re.S).group(1)
    cells = re.findall(r'<td[^>]*>([^<]*)</td>', total)
    assert cells[:3] == ['1', '0', '0.00%'] and cells[3:5] == ['1', '100.00%'] and cells[5:] == ['6', '6', '6.00']


def test_examinee_reviews_own_answers(site, cycle):
    exam_id = cycle['exam_id']
    rid = reply_row(site, exam_id, cycle['uid'])[0]
    s, _ = site.login('ks01', '123')
    url = site.url('User_ExamLog_UserReply.aspx?ExamReplyLogID=%d&ExamLogID=%d' % (rid, exam_id))
    r = s.get(url, headers={'Referer': site.url('User_Index.aspx')})
    assert '考生甲' in r.text and '<font color=red>B</font>' in r.text and '心脏有四个腔' in r.text


def test_hand_in_refused(site, cycle):
    exam_id = cycle['exam_id']
    # 已交卷后不能再交
    s, _ = site.login('ks01', '123')
    r = s.post(site.url('Exam_Test_Deal.aspx?ExamLogID=%d&UserID=%d' % (exam_id, cycle['uid'])),
               data={'Score_1_ATEST_11_0_1_ATEST_1': '3', 'Reply_1_ATEST_11_0_1_ATEST_1': 'A'})
    assert '你已经交卷，不能再进行考试' in r.text
    # 未被加入考试的考生
    uid = add_examinee(site, 'ks04', '考生丁')
    s, _ = site.login('ks04', '123')
    r = s.post(site.url('Exam_Test_Deal.aspx?ExamLogID=%d&UserID=%d' % (exam_id, uid)),
               data={'Score_1_ATEST_11_0_1_ATEST_1': '3', 'Reply_1_ATEST_11_0_1_ATEST_1': 'A'})
    assert '您不在此次考试的允许名单中' in r.text
    assert reply_row(site, exam_id, uid) is None
    # 考试结束 5 分钟之后交卷：此次考试无效，不记成绩
    late = make_exam(site, '已结束的考试', start=-120, end=-6)
    admin, _ = site.login()
    uid5 = add_examinee(site, 'ks05', '考生戊')
    enrol(site, admin, late, uid5)
    s, _ = site.login('ks05', '123')
    r = s.post(site.url('Exam_Test_Deal.aspx?ExamLogID=%d&UserID=%d' % (late, uid5)),
               data={'Score_1_ATEST_11_0_1_ATEST_1': '3', 'Reply_1_ATEST_11_0_1_ATEST_1': 'A'})
    assert '您已经超过了交卷时间，此次考试无效' in r.text
    assert reply_row(site, late, uid5)[1:] == (0.0, 'FALSE')
    assert not os.path.exists(os.path.join(site.path, 'ExamLog', 'ExamLog_%d_%d.db' % (late, reply_row(site, late, uid5)[0])))
    # 开考页面同样拒绝
    r = s.get(site.url('Exam_Test.aspx?ExamLogID=%d' % late))
    assert '您已经超过了交卷时间，不能进行考试' in r.text


def test_retest_clears_the_answers(site, cycle):
    admin, exam_id = cycle['admin'], cycle['exam_id']
    exam2 = make_exam(site, '重考考试')
    uid = add_examinee(site, 'ks06', '考生己')
    enrol(site, admin, exam2, uid)
    s, _ = site.login('ks06', '123')
    hand_in(site, s, exam2, uid, {1: 'A', 2: 'C', 3: 'A', 4: 'B'})
    rid, score, done = reply_row(site, exam2, uid)
    assert (score, done) == (10.0, 'TRUE')
    answers = os.path.join(site.path, 'ExamLog', 'ExamLog_%d_%d.db' % (exam2, rid))
    assert os.path.exists(answers)
    r = admin.get(site.url('Admin_ExamLog_User.aspx?Action=retest&ExamReplyLogID=%d&page=1&ExamLogID=%d' % (rid, exam2)))
    assert r.status_code == 200
    assert reply_row(site, exam2, uid)[1:] == (0.0, 'FALSE') and not os.path.exists(answers)
    r = admin.get(site.url('Admin_ExamLog_User.aspx?Action=del&ExamReplyLogID=%d&page=1&ExamLogID=%d' % (rid, exam2)))
    assert reply_row(site, exam2, uid) is None and '考生己' not in r.text
