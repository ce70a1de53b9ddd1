"""随机命题：管理员添加考生，考生抽题答卷、交卷，阅卷得分、手工阅卷、成绩单与成绩分析，重新考试与删除考生。

随机试卷本身（RandExamLog、抽题范围 RandExamRange、必选题文件 ExamMaindb/RandExamLogTest_<id>.db）
按设置页面写入的样子直接写进测试副本的数据库。"""
import datetime
import hashlib
import os
import re
import sqlite3

import pytest

from conftest import post_form

# 题库中的题：(题干, 答案)；题干唯一，考生按题干作答
A_TESTS = [('单选题甲', 'A'), ('单选题乙', 'B'), ('单选题丙', 'C'), ('单选题丁', 'D'), ('单选题戊', 'E')]
PD_TESTS = [('判断题甲', 'A'), ('判断题乙', 'B'), ('判断题丙', 'A')]
MANDATORY = '单选题丁'          # 必选题（题库中 ATestid=4，在试卷文件中是第 1 题）
A_SCORE, PD_SCORE = 2, 1         # 每题分数
A_NUM, PD_NUM = 2, 2             # 两条抽题规则各抽几题


def now(minutes=0):
    return (datetime.datetime.now() + datetime.timedelta(minutes=minutes)).strftime('%Y-%m-%d %H:%M:%S')


def add_user(con, user_no, office_id=1, password='123'):
    cur = con.execute("INSERT INTO TestUser (UserNO,UserName,UserPSW,UserPower,UserKindID,OfficeID,DutyID) "
                      "VALUES (?,?,?,2,1,?,1)", (user_no, '考生' + user_no, hashlib.md5(password.encode()).hexdigest(), office_id))
    return cur.lastrowid


def add_bank_tests(site):
    """单选题（StyleID 1）与判断题（StyleID 7）写进题库文件，第一章（Cptid 1000）。"""
    con = site.db('TKdb/YXJC.dll')
    for i, (title, answer) in enumerate(A_TESTS, 1):
        con.execute("INSERT INTO ATest (ATestid,Maintitle,A,B,C,D,E,Answer,ItemNum) VALUES (?,?,'甲','乙','丙','丁','戊',?,5)", (i, title, answer))
        con.execute("INSERT INTO AllTest (TableName,TableID,StyleID,Cptid,Sbjid,SrcID) VALUES ('ATEST',?,1,1000,1,1)", (i,))
    for i, (title, answer) in enumerate(PD_TESTS, 1):
        con.execute("INSERT INTO PDTest (PDTestid,MainTitle,A,B,Answer) VALUES (?,?,'对','错',?)", (i, title, answer))
        con.execute("INSERT INTO AllTest (TableName,TableID,StyleID,Cptid,Sbjid,SrcID) VALUES ('PDTEST',?,7,1000,1,1)", (i,))
    con.commit()
    con.close()


def write_mandatory_file(site, exam_id):
    """必选题文件：表结构同 ExamLogdb.CreateExamLogTest，内容同 RandExamLogTestdb.TryInsertToExamLagTextdb 的复制。"""
    path = os.path.join(site.path, 'ExamMaindb', 'RandExamLogTest_%d.db' % exam_id)
    con = sqlite3.connect(path)
    con.executescript("""
CREATE TABLE AllTest (AllTestid INTEGER NOT NULL PRIMARY KEY,TableName VARCHAR(20) NOT NULL,[TableID] INTEGER NOT NULL,StyleID INTEGER NOT NULL, CptID INTEGER NOT NULL,EplID INTEGER DEFAULT -1 NOT NULL,Imgid INTEGER DEFAULT -1 NOT NULL,New INTEGER DEFAULT -1 NOT NULL,OrderID INTEGER DEFAULT 1 NOT NULL,TestedNum INTEGER DEFAULT 0 NOT NULL,IsFav BOOLEAN DEFAULT FALSE NOT NULL, Star INTEGER DEFAULT 0 NOT NULL,UserNoteID INTEGER DEFAULT -1 NOT NULL,IsRight BOOLEAN DEFAULT FALSE NOT NULL,SbjID INTEGER DEFAULT -1 NOT NULL,SrcID INTEGER DEFAULT -1 NOT NULL,BookInfoID INTEGER DEFAULT -1 NOT NULL,OldTestNum INTEGER DEFAULT -1 NOT NULL,BeginPageNum INTEGER DEFAULT -1 NOT NULL,BaseCptID INTEGER DEFAULT -1 NOT NULL,Difficulty VARCHAR(20),TKID INTEGER NOT NULL,OldAllTestid INTEGER NOT NULL,[OldTableID] INTEGER NOT NULL);
CREATE TABLE ATest (ATestid INTEGER NOT NULL PRIMARY KEY,Maintitle TEXT,A VARCHAR(400),B VARCHAR(400),C VARCHAR(400),D VARCHAR(400),E VARCHAR(400),F VARCHAR(400),Answer VARCHAR(1) NOT NULL,ItemNum INTEGER NOT NULL);
CREATE TABLE PDTest (PDTestid INTEGER NOT NULL PRIMARY KEY,MainTitle VARCHAR(400),A VARCHAR(10),B VARCHAR(10),Answer VARCHAR(1) NOT NULL);
CREATE TABLE Explain (Eplid INTEGER NOT NULL PRIMARY KEY,Explain TEXT,Imgid INTEGER DEFAULT -1 NOT NULL,TableName VARCHAR(20) NOT NULL,[TableID] INTEGER NOT NULL);
CREATE TABLE Style (StyleID INTEGER NOT NULL PRIMARY KEY,Style VARCHAR(40) NOT NULL,Explain VARCHAR(400),Score FLOAT DEFAULT 1 NOT NULL,Type VARCHAR(20) NOT NULL,Sortid INTEGER DEFAULT 1 NOT NULL,Enabled BOOLEAN DEFAULT TRUE NOT NULL,TKID INTEGER NOT NULL,OldStyleID INTEGER NOT NULL);
""")
    old_id = [t for t, _ in A_TESTS].index(MANDATORY) + 1
    con.execute("INSERT INTO Style VALUES (1,'A1/A2型题','单选题',?,'ATEST',1.1,'TRUE',1,1)", (A_SCORE,))
    con.execute("INSERT INTO ATest VALUES (1,?,'甲','乙','丙','丁','戊','',?,5)", (MANDATORY, dict(A_TESTS)[MANDATORY]))
    con.execute("INSERT INTO AllTest (AllTestid,TableName,TableID,StyleID,CptID,IsFav,IsRight,SbjID,SrcID,Difficulty,TKID,OldAllTestid,OldTableID) "
                "VALUES (1,'ATEST',1,1,1000,'FALSE','FALSE',1,1,'',1,?,?)", (old_id, old_id))
    con.commit()
    con.close()


@pytest.fixture(scope='module')
def exam(site):
    """一场正在进行的随机考试：单选题抽 2 题、判断题抽 2 题，另有 1 道必选单选题；考生 ks01 与 ks02 在“内科”。"""
    add_bank_tests(site)
    con = site.db()
    con.execute("INSERT INTO Office (OfficeID,Office,SortID) VALUES (2,'内科',1)")
    cur = con.execute("INSERT INTO RandExamLog (ExamName,ExamStartTime,ExamEndTime,ExamMinutes,IsExamEnd,AddUserID,AddTime,IsOpenScore) "
                      "VALUES ('随机测验一',?,?,60,'FALSE',1,?,'TRUE')", (now(-60), now(120), now()))
    exam_id = cur.lastrowid
    for style_id, num, style, explain, typ, score in ((1, A_NUM, 'A1/A2型题', '单选题', 'ATEST', A_SCORE),
                                                     (7, PD_NUM, '判断题', '判断题', 'PDTEST', PD_SCORE)):
        con.execute("INSERT INTO RandExamRange (RandExamLogID,Sbjid,Styleid,TestNum,Cptid,TKID,Style,Explain,Type,Sortid,Score) "
                    "VALUES (?,-1,?,?,-1,1,?,?,?,?,?)", (exam_id, style_id, num, style, explain, typ, style_id, score))
    users = {no: add_user(con, no, office_id=2) for no in ('ks01', 'ks02')}
    for i in range(25):                 # 用户多于 20 个：未授权时添加考生页只列出 5 个
        add_user(con, 'zz%02d' % i)
    con.commit()
    con.close()
    write_mandatory_file(site, exam_id)
    admin, _ = site.login()
    return dict(id=exam_id, users=users, admin=admin)


def reply_row(site, exam, user_no):
    con = site.db()
    row = con.execute("SELECT RandExamReplyLogID,UserScore,Score,TestNum,IsReplyEnd FROM RandExamReplyLog "
                      "WHERE RandExamLogID=? AND UserID=?", (exam['id'], exam['users'][user_no])).fetchone()
    con.close()
    return row


def examinee(site, user_no='ks01'):
    s = site.session()
    r = post_form(s, site.url('Login.aspx'), {'tbxUserNo': user_no, 'txbUserPSW': '123'}, 'btnLogin')
    assert 'Login.aspx' not in r.url
    return s


def questions(text):
    """试卷中的题：题干 -> 回答用的字段名（Reply_<AllTestid>_<表>_<TableID>_...）。"""
    found = re.findall(r"<span id=color_(\S+) name=color_\S+ style='color: #000000'>(.*?)</span>", text)
    return {title: 'Reply_' + key for key, title in found}


def test_admin_enrols_within_the_trial_limit(site, exam):
    url = site.url('Admin_RandExamLog_UserAdd.aspx?RandExamLogID=%d' % exam['id'])
    page = exam['admin'].get(url)
    assert '随机测验一' in page.text
    listed = re.findall(r'name="cbbUserID_(\d+)"', page.text)
    assert len(listed) == 5                              # 27 个用户，只列 5 个
    ks01, ks02 = str(exam['users']['ks01']), str(exam['users']['ks02'])
    assert ks01 in listed and ks02 in listed
    r = post_form(exam['admin'], url, {'cbbUserID_' + ks01: ks01, 'cbbUserID_' + ks02: ks02}, 'btnAddSelectUser', page=page)
    assert '成功添加指定的考生' in r.text
    assert reply_row(site, exam, 'ks01')[4] == 'FALSE' and reply_row(site, exam, 'ks02') is not None
    # 已加入的考生不再列出；考生名单页列出他们
    assert 'cbbUserID_' + ks01 not in exam['admin'].get(url).text
    lst = exam['admin'].get(site.url('Admin_RandExamLog_User.aspx?RandExamLogID=%d' % exam['id'])).text
    assert '考生ks01' in lst and '考生ks02' in lst


def test_examinee_sits_the_drawn_paper_and_hands_in(site, exam):
    s = examinee(site)
    link = "RandExam_Test.aspx?RandExamLogID=%d" % exam['id']
    assert "href='%s'" % link in s.get(site.url('AllExam.aspx')).text   # 我的考试列出这场随机考试
    paper = s.get(site.url(link))
    assert '随机测验一' in paper.text and 'var Seconds=' in paper.text
    assert "action='RandExam_Test_Deal.aspx?RandExamLogID=%d&UserID=%d'" % (exam['id'], exam['users']['ks01']) in paper.text
    qs = questions(paper.text)
    a_titles = [t for t in qs if t in dict(A_TESTS)]
    pd_titles = [t for t in qs if t in dict(PD_TESTS)]
    assert MANDATORY in a_titles                          # 必选题在卷中
    assert len(a_titles) == A_NUM + 1 and len(pd_titles) == PD_NUM  # 每条规则抽的题数，且不与必选题重复
    assert reply_row(site, exam, 'ks01')[4] == 'FALSE'
    con = site.db()
    assert con.execute("SELECT ReplyStartTime FROM RandExamReplyLog WHERE UserID=?", (exam['users']['ks01'],)).fetchone()[0]
    con.close()

    # 单选题全对，判断题错一题
    keys = dict(A_TESTS + PD_TESTS)
    wrong = pd_titles[0]
    form = {k: v for k, v in re.findall(r"<input name='((?:Score|Answer)_[^']*)' type='hidden' id='[^']*' value='([^']*)'", paper.text)}
    form['AllTestIDs'] = re.search(r"name='AllTestIDs' id='AllTestIDs' value='([^']*)'", paper.text).group(1)
    assert len(set(form['AllTestIDs'].split(','))) == A_NUM + 1 + PD_NUM     # 各组的题都在交卷的题目编号中
    for title, name in qs.items():
        form[name] = ('B' if keys[title] == 'A' else 'A') if title == wrong else keys[title]
    deal = site.url('RandExam_Test_Deal.aspx?RandExamLogID=%d&UserID=%d' % (exam['id'], exam['users']['ks01']))
    # 未登录的请求不能替考生交卷；改高的每题分数不算，按本次考试的题型分数计
    assert '请登录后再进行答题' in site.session().post(deal, data=form).text
    assert reply_row(site, exam, 'ks01')[4] == 'FALSE'
    form[next(k for k in form if k.startswith('Score_'))] = '100'
    r = s.post(deal, data=form)
    assert '恭喜，您的考试成绩如下' in r.text and '合计' in r.text
    exam['form'], exam['deal'] = form, deal

    rid, user_score, score, num, end = reply_row(site, exam, 'ks01')
    assert end == 'TRUE'
    assert num == A_NUM + 1 + PD_NUM
    assert score == (A_NUM + 1) * A_SCORE + PD_NUM * PD_SCORE
    assert user_score == score - PD_SCORE                 # 按标准答案：只有错的那道判断题不得分
    assert os.path.exists(os.path.join(site.path, 'ExamMaindb', 'RandExamLogTest_%d_%d.db' % (exam['id'], rid)))
    answers = os.path.join(site.path, 'ExamLog', 'RandExamLog_%d_%d.db' % (exam['id'], rid))
    con = sqlite3.connect(answers)
    assert con.execute("SELECT COUNT(*), SUM(UserScore) FROM RandExamReplyDetailLog").fetchone() == (num, user_score)
    con.close()
    exam['rid'] = rid
    # 交卷后已退出登录
    assert '请登录后再进行答题' in s.get(site.url('RandExam_Test.aspx?RandExamLogID=%d' % exam['id'])).text


def test_second_hand_in_is_refused(site, exam):
    before = reply_row(site, exam, 'ks01')
    s = examinee(site)
    assert '你已经交卷，不能再进行考试' in s.get(site.url('RandExam_Test.aspx?RandExamLogID=%d' % exam['id'])).text
    r = s.post(exam['deal'], data=dict(exam['form'], **{k: 'B' for k in exam['form'] if k.startswith('Reply_')}))
    assert '你已经交卷，不能再进行考试' in r.text
    assert reply_row(site, exam, 'ks01') == before
    # 调试用的交卷页 TestExam 同样拒收，成绩不变
    r = s.post(site.url('TestExam.aspx?RandExamLogID=%d&UserID=%d' % (exam['id'], exam['users']['ks01'])),
               data=dict(exam['form'], **{k: 'B' for k in exam['form'] if k.startswith('Reply_')}))
    assert '你已经交卷，不能再进行考试' in r.text
    assert reply_row(site, exam, 'ks01') == before


def test_examinee_not_enrolled_is_refused(site, exam):
    con = site.db()
    add_user(con, 'ks09')
    con.commit()
    con.close()
    s = examinee(site, 'ks09')
    assert '您不在此次考试的允许名单中' in s.get(site.url('RandExam_Test.aspx?RandExamLogID=%d' % exam['id'])).text
    # 调试用的考试页不再代为登录
    assert '请登录后再进行答题' in site.session().get(site.url('RandExam_Test1.aspx')).text


def test_reply_and_manual_marking_change_the_total(site, exam):
    admin, eid, rid = exam['admin'], exam['id'], exam['rid']
    total = (A_NUM + 1) * A_SCORE + PD_NUM * PD_SCORE
    r = admin.get(site.url('Admin_RandExamLog_UserReply.aspx?RandExamLogID=%d&RandExamReplyLogID=%d' % (eid, rid)))
    assert '试卷总分：%g，用户得分：%g' % (total, total - PD_SCORE) in r.text
    assert MANDATORY in r.text and "<font color=red>" in r.text
    # 导出试卷：考生的卷子（含必选题）与其回答
    r = post_form(admin, site.url('Admin_ExamLog_ShowTest.aspx?RandExamLogID=%d&RandExamReplyLogID=%d' % (eid, rid)),
                  {'rdBtnLines': '1'}, 'btnLine')
    assert '随机测验一' in r.text and '考生ks01' in r.text
    assert re.search(MANDATORY + r'.*?用户答案：</B>D', r.text, re.S)

    url = site.url('Admin_RandExamLog_UserGrade.aspx?RandExamLogID=%d&RandExamReplyLogID=%d' % (eid, rid))
    page = admin.get(url)
    rows = re.findall(r'<tr>(.*?)</tr>', page.text, re.S)
    idx = [i for i, row in enumerate(rows[1:]) if '判断题' in row and '<td>0</td>' in row][0]
    edit = post_form(admin, url, {}, page=page, event_target='grvTest', event_argument='Edit$%d' % idx)
    box = re.search(r'<input type="text" value="0" name="([^"]+)"', edit.text).group(1)
    update = re.search(r"__doPostBack\(&#39;(grvTest\$[^&]+)&#39;,&#39;&#39;\)\">确定", edit.text).group(1)
    # 超过题型分值的分数被拒绝
    r = post_form(admin, url, {box: str(PD_SCORE + 5)}, page=edit, event_target=update)
    assert '分值太大' in r.text
    assert reply_row(site, exam, 'ks01')[1] == total - PD_SCORE
    r = post_form(admin, url, {box: str(PD_SCORE)}, page=edit, event_target=update)
    assert '用户得分：%g' % total in r.text
    assert reply_row(site, exam, 'ks01')[1] == total
    exam['total'] = total


def test_score_list_and_analysis_show_the_marked_total(site, exam):
    admin, eid, total = exam['admin'], exam['id'], exam['total']
    url = site.url('Admin_RandExamLog_Score.aspx?RandExamLogID=%d' % eid)
    r = post_form(admin, url, {'txbJGX': '6'}, 'btnAnalyse')
    assert '随机测验一　(总分：%g分)' % total in r.text
    rows = re.findall(r'<tr>(.*?)</tr>', r.text, re.S)
    ks01 = [row for row in rows if 'ks01' in row][0]
    assert '>%g<' % total in ks01 and '及格' in ks01 and '不及格' not in ks01
    ks02 = [row for row in rows if 'ks02' in row][0]
    assert '不及格' in ks02                                # 未考，0 分
    word = post_form(admin, url, {'txbJGX': '6'}, 'btnExportToWord')
    assert word.headers['Content-Type'].startswith('application/vnd.ms-word')
    assert '考生ks01'.encode('gb2312') in word.content

    url = site.url('Admin_RandExamLog_Analyse.aspx?RandExamLogID=%d' % eid)
    r = post_form(admin, url, {'txbJGX': '6'}, 'btnAnalyse')
    rows = [re.findall(r'<td[^>]*>(.*?)</td>', row) for row in re.findall(r'<tr>(.*?)</tr>', r.text, re.S)]
    office = [row for row in rows if row and row[0] == '内科'][0]
    # 科室、人数、不及格、不及格率、及格、及格率、最高、最低、平均
    assert office == ['内科', '2', '1', '50.00%', '1', '50.00%', '%g' % total, '0', '%.2f' % (total / 2)]
    assert [row for row in rows if row and row[0] == '合计'][0][1] == '2'
    word = post_form(admin, url, {'txbJGX': '6'}, 'btnExportToWord', page=r)
    assert word.headers['Content-Type'].startswith('application/vnd.ms-word')
    assert '内科'.encode('gb2312') in word.content


def test_export_all_papers_zipped(site, exam):
    url = site.url('Admin_RandExamLog_User.aspx?RandExamLogID=%d' % exam['id'])
    r = post_form(exam['admin'], url, {}, 'btnExportAll')
    assert r.content[:2] == b'PK'
    assert '随机测验一_ks01_考生ks01.doc'.encode() in r.content or '随机测验一_ks01_考生ks01.doc'.encode('gb2312') in r.content


def test_retest_and_delete_a_candidate(site, exam):
    admin, eid, rid = exam['admin'], exam['id'], exam['rid']
    # 用考生名单页给出的链接（带会话的操作令牌）
    lst = admin.get(site.url('Admin_RandExamLog_User.aspx?RandExamLogID=%d' % eid)).text
    token = re.search(r"Action=retest&RandExamReplyLogID=%d&page=\d+&RandExamLogID=%d&Token=(\w+)'" % (rid, eid), lst).group(1)
    base = 'Admin_RandExamLog_User.aspx?RandExamLogID=%d&RandExamReplyLogID=%d&Token=%s&Action=' % (eid, rid, token)
    admin.get(site.url(base + 'retest'))
    assert reply_row(site, exam, 'ks01')[1:] == (0, 0, 0, 'FALSE')
    assert not os.path.exists(os.path.join(site.path, 'ExamLog', 'RandExamLog_%d_%d.db' % (eid, rid)))
    assert not os.path.exists(os.path.join(site.path, 'ExamMaindb', 'RandExamLogTest_%d_%d.db' % (eid, rid)))
    # 重新考试后考生又能进入考试
    s = examinee(site)
    assert 'var Seconds=' in s.get(site.url('RandExam_Test.aspx?RandExamLogID=%d' % eid)).text
    # 调试用的交卷页 TestExam 同样按题型分数计分
    s.post(site.url('TestExam.aspx?RandExamLogID=%d&UserID=%d' % (eid, exam['users']['ks01'])), data=exam['form'])
    assert reply_row(site, exam, 'ks01')[2] == (A_NUM + 1) * A_SCORE + PD_NUM * PD_SCORE
    admin.get(site.url(base + 'del'))
    assert reply_row(site, exam, 'ks01') is None


def test_office_admin_adds_all_users_of_own_office(site, exam):
    """权限为 4 的科室管理员（内科）“添加所有考生”：加入本科室的 ks01、ks02，不加入别的科室的用户。"""
    con = site.db()
    head = add_user(con, 'kz04', office_id=2)
    con.execute("UPDATE TestUser SET UserPower=4 WHERE UserID=?", (head,))
    eid = con.execute("INSERT INTO RandExamLog (ExamName,ExamStartTime,ExamEndTime,ExamMinutes,IsExamEnd,AddUserID,AddTime,IsOpenScore) "
                      "VALUES ('科室随机测验',?,?,60,'FALSE',?,?,'TRUE')", (now(-60), now(120), head, now())).lastrowid
    con.commit()
    con.close()
    write_mandatory_file(site, eid)
    s, _ = site.login('kz04', '123')
    r = post_form(s, site.url('Admin_RandExamLog_UserAdd.aspx?RandExamLogID=%d' % eid), {}, 'btnAddAllUser')
    assert '成功添加所有考生' in r.text
    con = site.db()
    offices = [o for (o,) in con.execute("SELECT U.OfficeID FROM RandExamReplyLog R JOIN TestUser U ON R.UserID=U.UserID "
                                         "WHERE R.RandExamLogID=? AND R.UserID IN (?,?)", (eid, exam['users']['ks01'], exam['users']['ks02']))]
    others = con.execute("SELECT COUNT(*) FROM RandExamReplyLog R JOIN TestUser U ON R.UserID=U.UserID "
                         "WHERE R.RandExamLogID=? AND U.OfficeID<>2", (eid,)).fetchone()[0]
    con.close()
    assert offices == [2, 2] and others == 0
