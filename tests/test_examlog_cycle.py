"""统一命题（ExamLog）的考试与阅卷：添加考生、考生参加考试并交卷、答题情况、手工阅卷、成绩与分析、拒收交卷。"""
import datetime
import hashlib
import html
import io
import os
import re
import zipfile

import pytest

from conftest import post_form
from test_examlog_setup import ATEST_KEY, PDTEST_KEY, make_exam as setup_exam, paper


def now(delta_minutes=0):
    t = datetime.datetime.now() + datetime.timedelta(minutes=delta_minutes)
    return t.strftime('%Y-%m-%d %H:%M:%S')


def make_exam(site, admin, name, start=-60, end=60, **extra):
    """管理员经设置页面（test_examlog_setup.make_exam）建立试卷：单选题、判断题各 5 道。"""
    return setup_exam(site, admin, name, start=now(start), end=now(end), **extra)


def paper_key(site, exam_id):
    """试卷中的题：AllTestid -> (题型, 题干, 按题库答案表得出的正确答案)。"""
    con = paper(site, exam_id)
    rows = con.execute("SELECT A.AllTestid, A.TableName, IFNULL(B.Maintitle, C.MainTitle) FROM AllTest A"
                       " LEFT JOIN ATest B ON A.TableName='ATEST' AND A.TableID=B.ATestid"
                       " LEFT JOIN PDTest C ON A.TableName='PDTEST' AND A.TableID=C.PDTestid ORDER BY A.AllTestid").fetchall()
    con.close()
    key = {}
    for all_id, table, title in rows:
        n = int(re.search(r'\d+$', title).group(0))
        key[all_id] = (table, title, (ATEST_KEY if table == 'ATEST' else PDTEST_KEY)[n - 1])
    return key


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


def hand_in(site, s, exam_id, uid, replies, score=None):
    """打开 Exam_Test，按页面给出的表单字段作答（replies: AllTestid -> 选项），提交到表单的 action。"""
    page = s.get(site.url('Exam_Test.aspx?ExamLogID=%d' % exam_id), headers={'Referer': site.url('AllExam.aspx')})
    assert page.status_code == 200, page.text
    m = re.search(r"<form id='form1' name='form1' action='([^']*)'", page.text)
    assert m, page.text
    action = html.unescape(m.group(1))
    data = {}
    for name, value in re.findall(r"<input name='(Score_[^']*)' type='hidden' id='[^']*' value='([^']*)'", page.text):
        data[name] = score or value
    for all_id, choice in replies.items():
        names = set(re.findall(r"name='(Reply_%d_[^']*)'" % all_id, page.text))
        assert len(names) == 1, page.text
        data[names.pop()] = choice
    return page, s.post(site.url(action), data=data, headers={'Referer': site.url('Exam_Test.aspx')})


def wrong(table, answer):
    return ('B' if answer == 'A' else 'A') if table == 'PDTEST' else ('E' if answer != 'E' else 'A')


@pytest.fixture(scope='module')
def cycle(site):
    """管理员建立试卷（单选题每题 3 分、判断题每题 1 分，满分 20）并添加考生；考生答对两道单选题、一道判断题，
    答错其余（一道判断题不答）后交卷。"""
    admin, _ = site.login()
    exam_id = make_exam(site, admin, '内科三基考试', cbIsOpenScore='on', cbIsViewDetailTest='on')
    # 单选题分值改为 3，如 Admin_ExamStyle 所存（试卷库 Style.Score 与 ExamLog.Score）
    con = paper(site, exam_id)
    con.execute("UPDATE Style SET Score=3 WHERE Type='ATEST'")
    con.commit()
    con.close()
    con = site.db()
    con.execute("UPDATE ExamLog SET Score=20 WHERE ExamLogID=?", (exam_id,))
    con.commit()
    con.close()
    key = paper_key(site, exam_id)
    a_ids = [i for i in sorted(key) if key[i][0] == 'ATEST']
    p_ids = [i for i in sorted(key) if key[i][0] == 'PDTEST']
    replies = {i: key[i][2] for i in a_ids[:2] + p_ids[:1]}
    replies.update({i: wrong(key[i][0], key[i][2]) for i in a_ids[2:] + p_ids[1:4]})
    uid = add_examinee(site, 'ks01', '考生甲')
    enrol(site, admin, exam_id, uid)
    s, _ = site.login('ks01', '123')
    page, result = hand_in(site, s, exam_id, uid, replies)
    return dict(exam_id=exam_id, uid=uid, admin=admin, page=page, result=result, examinee=s,
                key=key, replies=replies, wrong_a=a_ids[2])


def test_enrol_examinee(site):
    admin, _ = site.login()
    exam_id = make_exam(site, admin, '报名考试')
    uid = add_examinee(site, 'ks02', '考生乙')
    add_examinee(site, 'xx09', '旁人')
    # 按编号查询后勾选添加；添加后按原查询条件刷新名单
    url = site.url('Admin_ExamLog_UserAdd.aspx?ExamLogID=%d' % exam_id)
    found = post_form(admin, url, {'txbUserNO': 'ks02'}, 'btnFind')
    assert '查询到1条符合条件的数据' in found.text and 'cbbUserID_%d' % uid in found.text and '旁人' not in found.text
    r = post_form(admin, url, {'cbbUserID_%d' % uid: str(uid)}, 'btnAddSelectUser', page=found)
    assert '成功添加指定的考生' in r.text and '查询到0条符合条件的数据' in r.text
    assert reply_row(site, exam_id, uid)[2] == 'FALSE'
    r = admin.get(site.url('Admin_ExamLog_User.aspx?ExamLogID=%d' % exam_id))
    assert '报名考试' in r.text and '考生乙' in r.text and '考生交卷后才能察看其答题情况' in r.text
    # 已加入的考生不再出现在可选名单中
    r = admin.get(site.url('Admin_ExamLog_UserAdd.aspx?ExamLogID=%d' % exam_id))
    assert 'cbbUserID_%d' % uid not in r.text


def test_sit_and_hand_in(site, cycle):
    page, result, key, replies = cycle['page'], cycle['result'], cycle['key'], cycle['replies']
    assert '内科三基考试' in page.text and 'var Seconds=' in page.text
    assert all(title in page.text for _, title, _ in key.values())
    assert result.status_code == 200, result.text
    assert '遗憾，您的考试成绩如下' in result.text
    total = re.search(r'<td[^>]*>合计</td>(.*?)</tr>', result.text, re.S).group(1)
    assert re.findall(r'<td[^>]*>([^<]*)</td>', total)[:4] == ['10', '3', '20', '7']
    row = reply_row(site, cycle['exam_id'], cycle['uid'])
    assert row[1] == 7.0 and row[2] == 'TRUE'  # 2 道单选题 x 3 分 + 1 道判断题 x 1 分
    # 交卷后考生已退出登录
    assert 'Login.aspx?ComeUrl=AllExam.aspx' in cycle['examinee'].get(site.url('AllExam.aspx')).text
    # 答题库写在 ExamLog/ 下，各题对错与得分按标准答案评定
    import sqlite3
    path = os.path.join(site.path, 'ExamLog', 'ExamLog_%d_%d.db' % (cycle['exam_id'], row[0]))
    con = sqlite3.connect(path)
    got = con.execute("SELECT AllTestid, Answer, Reply, Score, UserScore, IsRight FROM ExamReplyDetailLog ORDER BY AllTestid").fetchall()
    con.close()
    want = []
    for i in sorted(key):
        table, _, answer = key[i]
        score = 3.0 if table == 'ATEST' else 1.0
        reply = replies.get(i, '?')
        want.append((i, answer, reply, score, score if reply == answer else 0.0, 'TRUE' if reply == answer else 'FALSE'))
    assert got == want


def test_all_exam_lists_open_exams_only(site):
    admin, _ = site.login()
    exam_id = make_exam(site, admin, '外科考试')
    uid = add_examinee(site, 'ks03', '考生丙')
    enrol(site, admin, exam_id, uid)
    s = site.session()
    assert "Login.aspx?ComeUrl=AllExam.aspx" in s.get(site.url('AllExam.aspx')).text
    # 从题库菜单进入考生登录（TKID、TKName），登录后到 AllExam
    r = post_form(s, site.url('Login.aspx?TKID=1&TKName=YXJC'), {'tbxUserNo': 'ks03', 'txbUserPSW': '123'}, 'btnLogin')
    assert '/AllExam.aspx?TKID=1' in r.url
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
    bad = cycle['replies'][cycle['wrong_a']]
    title = cycle['key'][cycle['wrong_a']][1]
    rid = reply_row(site, exam_id, cycle['uid'])[0]
    r = admin.get(site.url('Admin_ExamLog_User.aspx?ExamLogID=%d' % exam_id))
    assert 'Admin_ExamLog_UserGrade.aspx?ExamReplyLogID=%d' % rid in r.text
    r = admin.get(site.url('Admin_ExamLog_UserReply.aspx?ExamReplyLogID=%d&ExamLogID=%d' % (rid, exam_id)))
    assert '试卷总分：20，用户得分：7' in r.text
    assert '<font color=red>%s</font>' % bad in r.text and title in r.text
    # 手工阅卷：答错的第 3 道单选题（表格第 3 行）给 2 分；超过题型分值 3 分的分数被拒绝
    url = site.url('Admin_ExamLog_UserGrade.aspx?ExamReplyLogID=%d&ExamLogID=%d' % (rid, exam_id))
    page = admin.get(url)
    assert '考生甲' in page.text
    page = post_form(admin, url, {}, page=page, event_target='grvTest', event_argument='Edit$2')
    assert re.search(r'<td>%s</td><td>%s</td><td>%s</td><td>3</td><td><input' % (title, cycle['key'][cycle['wrong_a']][2], bad), page.text)
    box = re.search(r'type="text" value="0" name="(grvTest\$[^"]*)"', page.text)
    assert box, page.text
    r = post_form(admin, url, {box.group(1): '9'}, page=page, event_target='grvTest', event_argument='Update$2')
    assert '分值太大' in r.text
    assert reply_row(site, exam_id, cycle['uid'])[1] == 7.0
    r = post_form(admin, url, {box.group(1): '2'}, page=page, event_target='grvTest', event_argument='Update$2')
    assert '用户得分：9' in r.text
    assert reply_row(site, exam_id, cycle['uid'])[1] == 9.0
    # 考生的整张试卷（含考生答案）与 Word 导出
    url = site.url('Admin_ExamLog_ShowTest.aspx?ExamReplyLogID=%d&ExamLogID=%d' % (rid, exam_id))
    r = post_form(admin, url, {'rdBtnLines': '1'}, 'btnLine')
    assert '考生甲' in r.text and '用户答案：</B>%s' % bad in r.text and '得分：<U>&nbsp;9&nbsp;' in r.text
    w = post_form(admin, url, {}, 'btnExport2Word', page=r)
    assert 'ms-word' in w.headers.get('Content-Type', '')
    assert title in w.content.decode('gb2312', 'replace')


def test_export_all_answer_sheets(site, cycle):
    admin, exam_id = cycle['admin'], cycle['exam_id']
    url = site.url('Admin_ExamLog_User.aspx?ExamLogID=%d' % exam_id)
    r = post_form(admin, url, {}, 'btnExportAll')
    z = zipfile.ZipFile(io.BytesIO(r.content))
    names = z.namelist()
    assert len(names) == 1 and names[0].endswith('_ks01_考生甲.doc'), names
    doc = z.read(names[0]).decode('utf-8')
    assert '用户答案：</B>%s' % cycle['replies'][cycle['wrong_a']] in doc and cycle['key'][cycle['wrong_a']][1] in doc


def test_score_list_and_analysis(site, cycle):
    admin, exam_id = cycle['admin'], cycle['exam_id']
    url = site.url('Admin_ExamLog_Score.aspx?ExamLogID=%d' % exam_id)
    r = post_form(admin, url, {'txbJGX': '9'}, 'btnAnalyse')
    assert '内科三基考试　(总分：20分)' in r.text
    row = re.search(r'<td[^>]*>ks01</td>.*?</tr>', r.text, re.S).group(0)
    assert '>9<' in row and '及格' in row and '不及格' not in row
    r = post_form(admin, url, {'txbJGX': '10'}, 'btnAnalyse')
    row = re.search(r'<td[^>]*>ks01</td>.*?</tr>', r.text, re.S).group(0)
    assert '不及格' in row
    w = post_form(admin, url, {'txbJGX': '10'}, 'btnExportToWord', page=r)
    assert 'ms-word' in w.headers.get('Content-Type', '') and '考生甲' in w.content.decode('gb2312', 'replace')
    url = site.url('Admin_ExamLog_Analyse.aspx?ExamLogID=%d' % exam_id)
    r = post_form(admin, url, {'txbJGX': '9'}, 'btnAnalyse')
    assert '内科三基考试　(总分：20分)' in r.text
    total = re.search(r'<td[^>]*>合计</td>(.*?)</tr>', r.text, re.S).group(1)
    cells = re.findall(r'<td[^>]*>([^<]*)</td>', total)
    assert cells == ['1', '0', '0.00%', '1', '100.00%', '9', '9', '9.00']


def test_examinee_reviews_own_answers(site, cycle):
    exam_id = cycle['exam_id']
    rid = reply_row(site, exam_id, cycle['uid'])[0]
    s, _ = site.login('ks01', '123')
    # 从考生菜单的“查看答卷”打开这份答卷
    menu = s.get(site.url('User_Left.aspx'), headers={'Referer': site.url('User_Index.aspx')})
    link = html.unescape(re.search(r'<a [^>]*href="([^"]*)"[^>]*>查看答卷', menu.text).group(1))
    assert link == 'User_ExamLog_UserReply.aspx?ExamReplyLogID=%d&ExamLogID=%d' % (rid, exam_id)
    r = s.get(site.url(link), headers={'Referer': menu.url})
    assert '考生甲' in r.text and '<font color=red>%s</font>' % cycle['replies'][cycle['wrong_a']] in r.text
    assert cycle['key'][cycle['wrong_a']][1] in r.text


def test_hand_in_refused(site, cycle):
    exam_id = cycle['exam_id']
    answer = {'Score_1_ATEST_1_0_1_ATEST_1': '3', 'Reply_1_ATEST_1_0_1_ATEST_1': 'A'}
    # 已交卷后不能再交
    s, _ = site.login('ks01', '123')
    r = s.post(site.url('Exam_Test_Deal.aspx?ExamLogID=%d&UserID=%d' % (exam_id, cycle['uid'])), data=answer)
    assert '你已经交卷，不能再进行考试' in r.text
    # 未被加入考试的考生
    uid = add_examinee(site, 'ks04', '考生丁')
    s, _ = site.login('ks04', '123')
    r = s.post(site.url('Exam_Test_Deal.aspx?ExamLogID=%d&UserID=%d' % (exam_id, uid)), data=answer)
    assert '您不在此次考试的允许名单中' in r.text
    assert reply_row(site, exam_id, uid) is None
    # 考试结束 5 分钟之后交卷：此次考试无效，不记成绩
    admin, _ = site.login()
    late = make_exam(site, admin, '已结束的考试', start=-120, end=-6)
    uid5 = add_examinee(site, 'ks05', '考生戊')
    enrol(site, admin, late, uid5)
    s, _ = site.login('ks05', '123')
    r = s.post(site.url('Exam_Test_Deal.aspx?ExamLogID=%d&UserID=%d' % (late, uid5)), data=answer)
    assert '您已经超过了交卷时间，此次考试无效' in r.text
    rid, score, done = reply_row(site, late, uid5)
    assert (score, done) == (0.0, 'FALSE')
    assert not os.path.exists(os.path.join(site.path, 'ExamLog', 'ExamLog_%d_%d.db' % (late, rid)))
    # 开考页面同样拒绝
    r = s.get(site.url('Exam_Test.aspx?ExamLogID=%d' % late))
    assert '您已经超过了交卷时间，不能进行考试' in r.text


def test_retest_and_delete_candidate(site):
    admin, _ = site.login()
    exam_id = make_exam(site, admin, '重考考试')
    key = paper_key(site, exam_id)
    uid = add_examinee(site, 'ks06', '考生己')
    enrol(site, admin, exam_id, uid)
    s, _ = site.login('ks06', '123')
    # 未登录的请求不能替考生交卷；改高的每题分数不算
    r = site.session().post(site.url('Exam_Test_Deal.aspx?ExamLogID=%d&UserID=%d' % (exam_id, uid)), data={})
    assert '请登录后再进行答题' in r.text and reply_row(site, exam_id, uid)[2] == 'FALSE'
    _, r = hand_in(site, s, exam_id, uid, {i: key[i][2] for i in key}, score='100')
    assert '考试结束，您的考试成绩提交成功。' in r.text and '合计' not in r.text  # 不公开成绩
    rid, score, done = reply_row(site, exam_id, uid)
    assert (score, done) == (10.0, 'TRUE')
    answers = os.path.join(site.path, 'ExamLog', 'ExamLog_%d_%d.db' % (exam_id, rid))
    assert os.path.exists(answers)
    # 用考生名单页给出的链接（带会话的操作令牌）
    lst = admin.get(site.url('Admin_ExamLog_User.aspx?ExamLogID=%d' % exam_id)).text
    link = "Admin_ExamLog_User.aspx?Action=%s&ExamReplyLogID={0}&page=1&ExamLogID={1}&Token=".format(rid, exam_id)
    token = re.search(re.escape(link % 'retest') + r"(\w+)'", lst).group(1)
    r = admin.get(site.url(link % 'retest' + token))
    assert r.status_code == 200
    assert reply_row(site, exam_id, uid)[1:] == (0.0, 'FALSE') and not os.path.exists(answers)
    r = admin.get(site.url(link % 'del' + token))
    assert reply_row(site, exam_id, uid) is None and '考生己' not in r.text


def test_office_admin_adds_all_users_of_own_office(site):
    """权限为 4 的科室管理员“添加所有考生”：加入本科室的用户，不加入别的科室的用户。"""
    con = site.db()
    con.execute("INSERT INTO Office (OfficeID, Office, SortID) VALUES (2, '外科', 1)")
    con.commit()
    con.close()
    head = add_examinee(site, 'kz04', '科主任')
    near, far = add_examinee(site, 'kz01', '本科室考生'), add_examinee(site, 'kz02', '别科室考生')
    con = site.db()
    con.execute("UPDATE TestUser SET UserPower=4 WHERE UserID=?", (head,))
    con.execute("UPDATE TestUser SET OfficeID=2 WHERE UserID IN (?, ?)", (head, near))
    con.commit()
    con.close()
    s, _ = site.login('kz04', '123')
    exam_id = make_exam(site, s, '科室考试')
    r = post_form(s, site.url('Admin_ExamLog_UserAdd.aspx?ExamLogID=%d' % exam_id), {}, 'btnAddAllUser')
    assert '成功添加所有考生' in r.text
    assert reply_row(site, exam_id, near) is not None and reply_row(site, exam_id, far) is None
